Shader "Interference/Single" {}
