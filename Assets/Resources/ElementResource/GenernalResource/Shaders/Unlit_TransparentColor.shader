Shader "Unlit/TransparentColor" {}
