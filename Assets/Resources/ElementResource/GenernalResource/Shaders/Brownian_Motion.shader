Shader "Brownian/Motion" {}
